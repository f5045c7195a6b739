-- The backstage schema (MariaDB). Every table carries the columns that DataviewService.save writes:
-- created_at, updated_at, create_administrator_id, modify_administrator_id.
SET NAMES utf8mb4;

CREATE TABLE allelor_administrators (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  account VARCHAR(50) NULL,
  email VARCHAR(100) NULL,
  password VARCHAR(100) NULL,
  nick_name VARCHAR(100) NULL,
  avatar_path VARCHAR(250) NULL,
  is_super CHAR(1) NOT NULL DEFAULT '0',
  error_count INT NOT NULL DEFAULT 0,
  is_lock CHAR(1) NOT NULL DEFAULT '0',
  unlock_datetime DATETIME NULL,
  valid TINYINT NOT NULL DEFAULT 1,
  is_delete TINYINT NOT NULL DEFAULT 0,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '系统管理员';

CREATE TABLE allelor_roles (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  parent_role_id BIGINT NULL,
  `desc` VARCHAR(100) NULL,
  valid TINYINT NOT NULL DEFAULT 1,
  is_delete TINYINT NOT NULL DEFAULT 0,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '系统角色';

CREATE TABLE allelor_administrator_roles (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  role_id BIGINT NULL,
  administrator_id BIGINT NULL,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '系统管理员角色';

CREATE TABLE allelor_pages (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  route VARCHAR(200) NULL,
  `desc` VARCHAR(100) NULL,
  code TEXT NULL,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '后台页面';

CREATE TABLE allelor_parts (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  `desc` VARCHAR(100) NULL,
  page_id BIGINT NULL,
  parent_id BIGINT NULL,
  location_shown CHAR(1) NULL,
  route VARCHAR(200) NULL,
  icon_name VARCHAR(100) NULL,
  sort_no INT NOT NULL DEFAULT 0,
  valid TINYINT NOT NULL DEFAULT 1,
  is_delete TINYINT NOT NULL DEFAULT 0,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '后台栏目';

CREATE TABLE allelor_role_part_rights (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  role_id BIGINT NULL,
  part_id BIGINT NULL,
  allow_add TINYINT NOT NULL DEFAULT 0,
  allow_update TINYINT NOT NULL DEFAULT 0,
  allow_delete TINYINT NOT NULL DEFAULT 0,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '角色栏目权限';

CREATE TABLE allelor_administrator_part_rights (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  administrator_id BIGINT NULL,
  part_id BIGINT NULL,
  allow_add TINYINT NULL,
  allow_update TINYINT NULL,
  allow_delete TINYINT NULL,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '管理员栏目权限';

CREATE TABLE allelor_extended_rights (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  part_id BIGINT NULL,
  `key` VARCHAR(100) NULL,
  `desc` VARCHAR(200) NULL,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '扩展权限';

CREATE TABLE allelor_role_extended_rights (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  role_id BIGINT NULL,
  extended_right_id BIGINT NULL,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '角色扩展权限';

CREATE TABLE allelor_administrator_extended_rights (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  administrator_id BIGINT NULL,
  extended_right_id BIGINT NULL,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '管理员扩展权限';

CREATE TABLE allelor_language (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  `desc` VARCHAR(100) NULL,
  is_default CHAR(1) NOT NULL DEFAULT '0',
  `key` VARCHAR(50) NULL,
  field_suffix VARCHAR(50) NULL,
  valid TINYINT NOT NULL DEFAULT 1,
  is_delete TINYINT NOT NULL DEFAULT 0,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '语言';

CREATE TABLE allelor_language_library (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  language_id BIGINT NULL,
  `key` VARCHAR(200) NULL,
  `value` TEXT NULL,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '语言库';

CREATE TABLE allelor_regions (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  code VARCHAR(20) NULL,
  parent_code VARCHAR(20) NULL,
  level INT NULL,
  `desc` VARCHAR(100) NULL,
  province_desc VARCHAR(50) NULL,
  city_desc VARCHAR(50) NULL,
  district_desc VARCHAR(50) NULL,
  town_desc VARCHAR(50) NULL,
  pinyin VARCHAR(200) NULL,
  jianpin VARCHAR(50) NULL,
  firstchar VARCHAR(10) NULL,
  tel_area_code VARCHAR(20) NULL,
  postal_code VARCHAR(20) NULL,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '区域';

CREATE TABLE allelor_dataviews (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(100) NULL,
  `desc` VARCHAR(200) NULL,
  define MEDIUMTEXT NULL,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '数据视图';

CREATE TABLE allelor_ip_whitelists (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  type CHAR(1) NOT NULL DEFAULT '0',
  ip VARCHAR(50) NULL,
  valid TINYINT NOT NULL DEFAULT 1,
  is_delete TINYINT NOT NULL DEFAULT 0,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT 'IP白名单';

CREATE TABLE allelor_sys_cfgs (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  `key` VARCHAR(100) NULL,
  `value` TEXT NULL,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '系统配置';

CREATE TABLE allelor_sys_logs (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  type CHAR(1) NULL,
  msg TEXT NULL,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '系统日志';

CREATE TABLE allelor_sys_operate_logs (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  type CHAR(1) NULL,
  content TEXT NULL,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '系统操作日志';

CREATE TABLE allelor_login_records (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  administrator_id BIGINT NULL,
  ip VARCHAR(50) NULL,
  status CHAR(1) NULL,
  memo VARCHAR(200) NULL,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '登录记录';

CREATE TABLE allelor_material_groups (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  parent_group_id BIGINT NULL,
  `desc` VARCHAR(200) NULL,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '素材分组';

CREATE TABLE allelor_materials (
  id BIGINT AUTO_INCREMENT PRIMARY KEY,
  material_group_id BIGINT NULL,
  type CHAR(1) NULL,
  `desc` VARCHAR(200) NULL,
  path VARCHAR(250) NULL,
  created_at DATETIME NULL, updated_at DATETIME NULL,
  create_administrator_id BIGINT NULL, modify_administrator_id BIGINT NULL
) COMMENT '素材';

-- Seed: the super administrator (account admin, password admin123, stored as its md5) and the backstage settings.
INSERT INTO allelor_administrators (account, email, password, nick_name, is_super, created_at)
VALUES ('admin', 'admin@localhost', '0192023a7bbd73250516f069df18b500', '超级管理员', '1', NOW());

INSERT INTO allelor_sys_cfgs (`key`, `value`, created_at)
VALUES ('allelor_backstage_cfg', '{"title":"Allelor 后台","accessUri":"http://127.0.0.1:5000/"}', NOW());
